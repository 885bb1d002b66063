#!/usr/bin/env bash
# Debian packages the service needs: Mono's runtime and libraries, its FastCGI server, nginx,
# the SMTP stand-in (aiosmtpd), the font the report stand-in writes PDFs with, and
# curl and pdftotext for the tests.
set -euo pipefail
DEBIAN_FRONTEND=noninteractive apt-get install -y -q \
  mono-runtime mono-fastcgi-server4 libmono-i18n4.0-all libmono-system-web4.0-cil \
  libmono-system-web-services4.0-cil libmono-system-web-extensions4.0-cil \
  libmono-system-servicemodel4.0a-cil libmono-system-data4.0-cil \
  libmono-system-data-datasetextensions4.0-cil libmono-system-xml-linq4.0-cil \
  libmono-system-runtime-serialization4.0-cil libmono-system-net-http4.0-cil \
  libmono-system-numerics4.0-cil libmono-microsoft-csharp4.0-cil \
  nginx-light python3-aiosmtpd fonts-dejavu-core curl poppler-utils
